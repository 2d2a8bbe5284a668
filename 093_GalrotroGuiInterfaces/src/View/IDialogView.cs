/*
 * A window that can be shown, hidden, brought to front or kept in the systray only. It also has a
 * startup window type, a write-only header and a read-write location.
 */
using System.Drawing;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IDialogView
    {
        void ShowInSystrayOnly();

        bool IsActiveView { get; set; }
        L0StartupWindowType ViewType { get; }
        string Header { set; }
        Point WindowsLocation { get; set; }

        string Name { get; }

        void BringToFront();

        void Show();

        void Hide();
    }
}
