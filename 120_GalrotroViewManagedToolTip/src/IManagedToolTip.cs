using System.Windows.Forms;

namespace Galrotro.Contracts.View
{
    /// <summary>
    /// A tooltip shared by the screens: captions per control, switched on and off as a whole.
    /// </summary>
    public interface IManagedToolTip
    {
        void SetToolTip(Control control, string caption);

        void RemoveToolTip(Control control);

        bool Active { get; set; }
    }

    /// <summary>
    /// Holds the screens' shared tooltip.
    /// </summary>
    public interface IManagedToolTipHandler
    {
        IManagedToolTip ToolTip { get; }
    }
}
