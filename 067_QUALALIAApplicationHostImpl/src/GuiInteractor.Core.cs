using System;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using QUALALIA.ApplicationHost.Impl.MessageLoop;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// The IGuiInteractor members: the core's view of the GUI, the systray connect, the program of
    /// a menu item and the power state changes.
    /// </summary>
    internal partial class GuiInteractor
    {
        public Galrotro.Core.Contracts.IGuiAdapter GuiAdapter { get; set; }

        public event Action<bool> PowerStateChanged
        {
            add { PowerStatusChecker.PowerStateChanged += value; }
            remove { PowerStatusChecker.PowerStateChanged -= value; }
        }

        public void ContextMenuNotificationConnect_Click()
        {
            serviceManager.ConnectFromSystray();
        }

        public IProgram GetProgramFromMenuItem(ToolStripMenuItem item)
        {
            return item.Tag as IProgram;
        }
    }
}
