/*
 * Lists software conflicts in a checked list and keeps its enabled and check states in step with
 * the page's manage and auto-resolve options. The list is loaded from a sequence of conflicts and
 * read back into view data by index.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;

namespace Galrotro.View.Options.Conflicts
{
	public partial class DetectedApplicationsControl : UserControl
	{
		#region Constructors

		public DetectedApplicationsControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		public void UpdateDetectedApplications(bool manageConflicts, bool autoResolve)
		{
			// When conflicts are unmanaged, the list is disabled and every item is unchecked. With
			// auto-resolve the list stays disabled but every item is checked. With individual
			// resolution the list is enabled and the check marks are left as they are.
			if (!manageConflicts)
			{
				lbApplications.Enabled = false;
				lbApplications.ClearSelected();
				CheckAllApplications(false);
				return;
			}

			lbApplications.Enabled = !autoResolve;

			if (autoResolve)
			{
				CheckAllApplications(true);
			}
		}

		public void SetDetectedConflicts(IEnumerable<IL2Conflict> conflicts)
		{
			lbApplications.Items.Clear();
			lbApplications.DisplayMember = "Name";

			foreach (IL2Conflict conflict in conflicts)
			{
				lbApplications.Items.Add(conflict, conflict.Deactivated);
			}
		}

		public void FillConflicts(ISoftwareConflictsViewData viewData)
		{
			for (int index = 0; index < lbApplications.Items.Count; index++)
			{
				IL2Conflict conflict = lbApplications.Items[index] as IL2Conflict;
				bool isChecked = lbApplications.CheckedIndices.Contains(index);
				viewData.AddConflict(conflict, isChecked);
			}
		}

		private void CheckAllApplications(bool checkedState)
		{
			int count = lbApplications.Items.Count;
			for (int index = 0; index < count; index++)
			{
				lbApplications.SetItemChecked(index, checkedState);
			}
		}

		#endregion
	}
}
