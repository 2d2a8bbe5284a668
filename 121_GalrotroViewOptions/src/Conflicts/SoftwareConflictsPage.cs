/*
 * Options page for software conflicts that pairs a list of detected applications with the manage,
 * auto and individual resolution choice. Values move in through SetViewData and out through
 * GetViewData. Every ConflictResolutionChanged from the resolution control re-applies the current
 * flags to the list, so changing the options enables, disables or bulk-checks the list entries.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Options.Conflicts
{
	public class SoftwareConflictsPage : OptionPage, ISoftwareConflictsView
	{
		private readonly DetectedApplicationsControl detectedApplicationsControl;
		private readonly SoftwareConflictsResolutionControl softwareConflictsResolutionControl;

		public SoftwareConflictsPage()
		{
			if (DesignMode)
			{
				return;
			}

			Header.Image = Images.ImgOptionsConflicts;
			Header.Text = Strings.PageConflictsTitle;

			// add View content
			detectedApplicationsControl = new DetectedApplicationsControl();
			OptionGroup group = AddGroup(Strings.lblDetectedProducts);
			group.SetContentControl(detectedApplicationsControl);
			// Replaces the Top docking that AddGroup has just applied, so this group fills the
			// page.
			group.Dock = DockStyle.Fill;

			softwareConflictsResolutionControl = new SoftwareConflictsResolutionControl();
			group = AddGroup(Strings.PageConflictsSubTitle);
			group.SetContentControl(softwareConflictsResolutionControl);

			// Unchecking the manage box clears both radios, which raises the event and disables
			// and unchecks the list. Checking the box again selects auto-resolve, which disables
			// the list and checks every entry.
			softwareConflictsResolutionControl.ConflictResolutionChanged += ((sender, e) =>
				{
					detectedApplicationsControl.UpdateDetectedApplications(
						ManageConflicts, AutoResolve);
				});
		}

		public void Init()
		{
			softwareConflictsResolutionControl.InitializeBeforeUse();
		}
		
		public void SetViewData(ISoftwareConflictsViewData viewData)
		{
			ManageConflicts = viewData.AreConflictsManaged;
			AutoResolve = viewData.IsAutomaticResolution;
			IndividualResolve = !viewData.IsAutomaticResolution;
			// Loaded after the flags, because setting them can raise the change event and
			// bulk-check the list, which would otherwise overwrite the Deactivated states just
			// loaded.
			detectedApplicationsControl.SetDetectedConflicts(viewData.Conflicts);			
		}

		public ISoftwareConflictsViewData GetViewData(ISoftwareConflictsViewData viewData)
		{
			viewData.AreConflictsManaged = ManageConflicts;
			viewData.IsAutomaticResolution = AutoResolve;
			detectedApplicationsControl.FillConflicts(viewData);
			return viewData;
		}

		public bool ManageConflicts
		{
			get { return softwareConflictsResolutionControl.ManageConflicts; }
			set { softwareConflictsResolutionControl.ManageConflicts = value; }
		}

		public bool AutoResolve
		{
			get { return softwareConflictsResolutionControl.AutoResolve; }
			set { softwareConflictsResolutionControl.AutoResolve = value; }
		}

		public bool IndividualResolve
		{
			get { return softwareConflictsResolutionControl.IndividualResolve; }
			set { softwareConflictsResolutionControl.IndividualResolve = value; }
		}

		#region IView Members

		bool IView.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		bool IView.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}

		#endregion
	}
}
