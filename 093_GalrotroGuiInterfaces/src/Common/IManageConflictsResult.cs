/*
 * Dialog outcome: the indexes of the deactivated conflicts, and the DialogResult.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IManageConflictsResult
    {
        ICollection<int> DeactivatedConflictIndexList { get; set; }
        DialogResult DialogResult { get; set; }
    }
}
