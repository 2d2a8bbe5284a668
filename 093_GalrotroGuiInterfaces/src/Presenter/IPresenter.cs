/*
 * Base presenter contract: a WinForms content control, a read-write active flag and a display
 * name.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IPresenter
    {
        Control ContentControl { get; }

        bool IsActive { set; get; }

        string DisplayName { get; }
    }
}
