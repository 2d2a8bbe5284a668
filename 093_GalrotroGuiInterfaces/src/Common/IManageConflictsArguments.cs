/*
 * Input for the conflict-management dialog: the owner form, the application name, the unresolved
 * conflicts, a first-detection flag, and the Result to fill.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IManageConflictsArguments
    {
        Form Owner { get; }
        string ApplicationName { get; }
        IEnumerable<IL2Conflict> UnresolvedConflicts { get; }
        bool FirstConflictDetection { get; }

        IManageConflictsResult Result { get; }

    }
}
