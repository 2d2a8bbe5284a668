/*
 * Input for the conflict-management option dialog: the owner form, the application name and the
 * Result to fill.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IChooseConflictManagementOptionArguments
    {
        Form Owner { get; }
        string ApplicationName { get; }

        IChooseConflictManagementOptionResult Result { get; }
    }
}
