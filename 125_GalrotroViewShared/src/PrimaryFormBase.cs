using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Base of the program's primary windows (the main and the view forms): the help context of
    /// what is shown and the window's place on the desktop.
    /// </summary>
    public abstract class PrimaryFormBase : Form
    {
        /// <summary>
        /// The help topic of what the window shows; empty when it names none.
        /// </summary>
        public virtual string HelpContext
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The window's position on the desktop, saved and restored per window name.
        /// </summary>
        public Point WindowsLocation
        {
            get { return DesktopLocation; }
            set { SetDesktopLocation(value.X, value.Y); }
        }
    }
}
