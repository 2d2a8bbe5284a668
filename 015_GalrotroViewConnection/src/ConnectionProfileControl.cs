using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// One connection profile of a module's row in the priorities list: its name; a click selects it, a double click
    /// asks for its edit dialog.
    /// </summary>
    internal sealed class ConnectionProfileControl : AntiAliasedLabel
    {
        internal ConnectionProfileControl(IConnectionProfile profile)
        {
            Profile = profile;
            Text = profile.Name;
            AutoSize = false;
            Height = 20;
            TextAlign = ContentAlignment.MiddleLeft;
            BackColor = Color.Transparent;
        }

        public IConnectionProfile Profile { get; private set; }

        internal bool Selected
        {
            set { BackColor = value ? Appearance.SelectedColor : Color.Transparent; }
        }
    }
}
