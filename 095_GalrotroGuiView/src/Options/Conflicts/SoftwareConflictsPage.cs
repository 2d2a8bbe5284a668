/*
 * Builds an options page with two groups: a list of detected conflicting products and a control
 * for choosing how conflicts are resolved. The page stores no flags of its own, because
 * ManageConflicts, AutoResolve and IndividualResolve read and write the resolution control.
 * SetViewData pushes the flags and the conflict list from the view data into the two controls.
 * GetViewData writes the flags back and lets the list fill in the conflicts. When the resolution
 * control raises its change event, the list is refreshed with the current flags, and Init prepares
 * the resolution control by calling its InitializeBeforeUse.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Conflicts
{
	/// <summary>
	/// Page which contains all information to software conflicts like a detected conflict list and 
	/// resolution.
	/// </summary>
	[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
		Justification = "Needs to reference stuff from everywhere." )]
	public class SoftwareConflictsPage : OptionPage, ISoftwareConflictsView
	{
		private readonly DetectedApplicationsControl  detectedApplicationsControl;
		private readonly SoftwareConflictsResolutionControl softwareConflictsResolutionControl;

		public SoftwareConflictsPage()
		{
			// In design mode the constructor stops here, so both controls stay null and no groups
			// are added.
			if ( this.DesignMode ) return;

			Header.Image = Images.ImgOptionsConflicts;
			Header.Text = Strings.PageConflictsTitle;

			OptionGroup detectedConflictsGroup;
			detectedApplicationsControl = new DetectedApplicationsControl();
			detectedConflictsGroup = AddGroup( Strings.lblDetectedProducts );
			detectedConflictsGroup.SetContentControl( detectedApplicationsControl );
			// Only the detected-products group fills the remaining space; the resolution group
			// keeps its default docking.
			detectedConflictsGroup.Dock = DockStyle.Fill;

			OptionGroup resolutionGroup;
			softwareConflictsResolutionControl = new SoftwareConflictsResolutionControl();
			resolutionGroup = AddGroup( Strings.PageConflictsSubTitle );
			resolutionGroup.SetContentControl( softwareConflictsResolutionControl );

			// pass the conflict resolution changes to the list
			softwareConflictsResolutionControl.ConflictResolutionChanged += ( sender, e ) =>
				detectedApplicationsControl.UpdateDetectedApplications( ManageConflicts, AutoResolve );
		}

		public void Init()
		{
			softwareConflictsResolutionControl.InitializeBeforeUse();
		}

		/// <summary>
		/// Sets some other software as conflict with galrotro software.
		/// </summary>
		/// <param name="viewData">
		/// The detected product
		/// </param>
		public void SetViewData( ISoftwareConflictsViewData viewData )
		{
			// The flags go into the resolution control first, because the list refresh below reads
			// them back through ManageConflicts and AutoResolve.
			ManageConflicts = viewData.AreConflictsManaged;
			AutoResolve = viewData.IsAutomaticResolution;
			// IndividualResolve is the inverse of automatic resolution, so IsAutomaticResolution
			// true sets AutoResolve true and IndividualResolve false.
			IndividualResolve = !viewData.IsAutomaticResolution;
			detectedApplicationsControl.SetDetectedConflicts( viewData.Conflicts ); 
			detectedApplicationsControl.UpdateDetectedApplications( ManageConflicts, AutoResolve );
		}

		/// <summary>
		/// Get Conflict View Data.
		/// </summary>
		/// <param name="viewData">
		/// Software Conflict view data
		/// </param>
		/// <returns>
		/// Software Conflict view data
		/// </returns>
		public ISoftwareConflictsViewData GetViewData( ISoftwareConflictsViewData viewData )
		{
			// Fills and returns the same object that was passed in rather than creating a new one.
			viewData.AreConflictsManaged = ManageConflicts;
			viewData.IsAutomaticResolution = AutoResolve;
			detectedApplicationsControl.FillConflicts( viewData );
			return viewData;
		}

		public bool ManageConflicts
		{
			get { return softwareConflictsResolutionControl.ManageConflicts ; }
			set { softwareConflictsResolutionControl.ManageConflicts = value; }
		}

		public bool AutoResolve
		{
			get { return softwareConflictsResolutionControl.AutoResolve; }
			set { softwareConflictsResolutionControl.AutoResolve = value; }
		}

		public bool IndividualResolve
		{
			get { return softwareConflictsResolutionControl.IndividualResolve ; }
			set { softwareConflictsResolutionControl.IndividualResolve = value; }
		}
	
		#region Explicit implementation of IView members - The DialogPage already implements these as public members.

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

		# endregion
	}
}
