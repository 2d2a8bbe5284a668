/*
 * Answer of the manage-conflicts dialog: the positions in the shown conflict list that the user
 * deactivated, plus the dialog result.
 */
namespace Galrotro.Gui.Model.SoftwareConflicts
{
    using System.Collections.Generic;
    using Galrotro.Gui.Interfaces.Common;
    using System.Windows.Forms;

    internal class ManageConflictsResult : IManageConflictsResult
    {
        public ICollection<int> DeactivatedConflictIndexList
        {
            get; set;
        }

        public DialogResult DialogResult
        {
            get; set;
        }
    }
}
